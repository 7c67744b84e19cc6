-- Loyalty card service data; every row is keyed by company (sifrapreduzeca). Safe to load again.
CREATE TABLE IF NOT EXISTS card (
    sifrapreduzeca int NOT NULL,
    cardno varchar(50) NOT NULL,
    barcode varchar(50),
    owner varchar(100),
    points numeric NOT NULL DEFAULT 0,
    fk_orgjed int,
    PRIMARY KEY (sifrapreduzeca, cardno)
);

CREATE TABLE IF NOT EXISTS card_transaction (
    id serial PRIMARY KEY,
    sifrapreduzeca int NOT NULL,
    cardno varchar(50) NOT NULL,
    transactiontype varchar(10) NOT NULL,
    amount numeric NOT NULL,
    points numeric NOT NULL,
    fk_oj int,
    brojkase int,
    fk_kasir int,
    id_racuna uuid,
    transactiondate timestamp NOT NULL
);

CREATE TABLE IF NOT EXISTS voucher (
    sifrapreduzeca int NOT NULL,
    voucher varchar(50) NOT NULL,
    status varchar(10) NOT NULL DEFAULT 'Active',
    value numeric NOT NULL,
    cardno varchar(50),
    fk_oj int,
    brojkase int,
    fk_kasir int,
    id_racuna uuid,
    changed timestamp,
    PRIMARY KEY (sifrapreduzeca, voucher)
);

CREATE TABLE IF NOT EXISTS message (
    jezik_id int NOT NULL,
    code varchar(30) NOT NULL,
    text varchar(200) NOT NULL,
    PRIMARY KEY (jezik_id, code)
);

INSERT INTO message VALUES
    (1, 'CardNotFound', 'Kartica nije pronađena.'),
    (1, 'CardNotValidHere', 'Kartica ne važi u ovoj organizacionoj jedinici.'),
    (1, 'VoucherNotFound', 'Vaučer nije pronađen.'),
    (1, 'VoucherUsed', 'Vaučer je već iskorišćen.'),
    (1, 'TransactionRecorded', 'Transakcija je već evidentirana.'),
    (2, 'CardNotFound', 'Card not found.'),
    (2, 'CardNotValidHere', 'Card is not valid in this organisation unit.'),
    (2, 'VoucherNotFound', 'Voucher not found.'),
    (2, 'VoucherUsed', 'Voucher already used.'),
    (2, 'TransactionRecorded', 'Transaction already recorded.')
ON CONFLICT DO NOTHING;
